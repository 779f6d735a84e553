-- Stand-in for the rows that the clinic and doctor servers write: clinic 1 has chat on, clinic 2 off;
-- clinic 1's users (c1 in two branches, c3 deleted) and doctor user d1 with its Doctor.
-- Run once the program has created the schema:
-- PGPASSWORD=postgres psql -h localhost -U postgres -d healthyplus -f stubs/seed.sql
INSERT INTO "ClinicConfigs" ("Id", "ClinicId", "TypeId", "Json") VALUES
    (1, 1, 1, '{"EnableChat": true}'),
    (2, 2, 1, '{"EnableChat": false}');
INSERT INTO "ClinicBranch" ("Id", "Name", "Code") VALUES (1, 'North', 'N1'), (2, 'South', NULL);
INSERT INTO "ClinicUsers" ("Id", "ClinicId", "Name", "GenderId", "Note", "Photo", "IsDeleted") VALUES
    ('c1', 1, 'Sara Ahmadi', 2, NULL, NULL, false),
    ('c2', 1, 'Reza Karimi', 1, 'Reception', NULL, false),
    ('c3', 1, 'Old Account', 1, NULL, NULL, true);
INSERT INTO "ClinicUserClinicBranch" ("Id", "ClinicUserId", "ClinicBranchId") VALUES (1, 'c1', 1), (2, 'c1', 2);
INSERT INTO "Doctor" ("Id", "Name", "GenderId", "Notes") VALUES (1, 'Dr. Mina Rahimi', 2, 'Cardiology');
INSERT INTO "DoctorUsers" ("Id", "ClinicId", "Photo", "IsDeleted", "DoctorId") VALUES ('d1', 1, NULL, false, 1);
